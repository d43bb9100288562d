-- StrokePleb: the everyday customer's taste. Each criterion is a condition over the painting's score that,
-- when it holds, makes the customer dislike the painting and say one of its lines.
function initialize()
  addCriteria("score.originality < 0.2", { "이 그림은 전에 본 적이 있어요.", "옆에 있는 그림을 베낀 것 아닌가요?" })
  addCriteria("score.colorComplexity < 0.02", { "좀 밋밋하지 않나요?", "색이 좀 더 필요해요." })
end

bidDialogue = { "마음에 들어요! 제 제안을 받아 주시겠어요?", "우리 집 복도에 걸면 멋지겠네요." }

function onEvaluatePainting(score, res)
  return res
end
